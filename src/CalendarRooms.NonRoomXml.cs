/*
 * Builds an XML string that lays out one item's query results as extra rows of a day-by-day board.
 * It runs a SQL text fetched from _mdb over the calendar's date range and files each returned row
 * into a per-day list, keyed by how many days its dtStart falls after _RoomCal.dtStart. Setting
 * flags from _mdb parameters and the calendar state go first under the NewDataSet root. Then one
 * Room element is written per slot of the busiest day, each holding one Day element per date. The
 * method reads the shared fields _RoomCal, _Token, _mdb and _ePeriodMode, so they must be set
 * before it is called.
 */
using System;
using System.Data;
using System.Windows.Forms;
using EZdb;
using EZCommon;
using EZMisc;

namespace MidaLia
{
    public partial class CalendarRooms : Form
    {
        /// <summary>
        /// Returns OuterXml of the built document; row N of every day's list becomes that day's
        /// entry in the Nth Room element, and days with fewer entries get a vacancy record for that
        /// Room instead.
        /// </summary>
        private string GetNonRoomXml()
        {
            TimeSpan ts = _RoomCal.dtEnd - _RoomCal.dtStart;
            // TimeSpan.Days truncates, so the range is inclusive of both ends: dtStart on the 1st
            // and dtEnd on the 7th give 6 + 1 = 7 day slots, indexed 0..6.
            int iDays = ts.Days + 1;
            // Each slot starts as null and gets an ArrayList only when a query row lands on that
            // day, so every later read must check for null.
            System.Array aItems = Array.CreateInstance(typeof(System.Collections.ArrayList), iDays);
            string sSql = _mdb.SQLQuery("RoomsBoard");
            sSql = _mdb.RemoveRemarks(sSql);
            // The stored text is split on '~' and only the second segment (index 1) is run, so the
            // text must contain at least one '~' or indexing throws.
            sSql = sSql.Split(Convert.ToChar("~"))[1];
            // Placeholders are replaced as plain text, so the SQL must spell them exactly as
            // written here; dates go in as yyyy-MM-dd so the substitution does not depend on the
            // UI culture.
            sSql = sSql.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
            sSql = sSql.Replace("@iItemId", _Token.iItemId.ToString());
            // In week mode @dtStart receives the end date, not the start date; the day loop
            // further down likewise skips slot 0 in that mode.
            if (_ePeriodMode == ePeriod_t.eWeek)
                sSql = sSql.Replace("@dtStart",_RoomCal.dtEnd.ToString("yyyy-MM-dd"));
            else
                sSql = sSql.Replace("@dtStart", _RoomCal.dtStart.ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@dtEnd", _RoomCal.dtEnd.ToString("yyyy-MM-dd"));

            DataSet dsResGraph = _mdb.ds(sSql);
            for (int row = 0; row < dsResGraph.Tables[0].Rows.Count; row++)
            {
                // Day offset of this row from the calendar start, truncated toward zero by
                // TimeSpan.Days; a row dated 3 days after dtStart goes to slot 3, and the offset
                // must fall within 0..iDays-1 or GetValue throws.
                TimeSpan ts1 = Convert.ToDateTime(dsResGraph.Tables[0].Rows[row]["dtStart"]) - _RoomCal.dtStart;
                int iDaySpan = ts1.Days;
                System.Collections.ArrayList aRoom = (System.Collections.ArrayList)aItems.GetValue(iDaySpan);
                // The first row for a day creates its list; the SetValue below stores it back into
                // the array, without which that first entry would be lost.
                if (aRoom == null) aRoom = new System.Collections.ArrayList();
                string sData;
                // Eleven fields are packed into one '~'-joined string in a fixed order (iItemId,
                // iOrderId, bPaid, iClientId, sClientName, bCoupon, bCouponRecieved, iRoomStatus,
                // iFlag, iBoardBase, sRemark); the Day builder below reads them back by index
                // 0..10, so both places must change together.
                sData = dsResGraph.Tables[0].Rows[row]["iItemId"].ToString() + "~" + dsResGraph.Tables[0].Rows[row]["iOrderId"].ToString() +
                    "~" + dsResGraph.Tables[0].Rows[row]["bPaid"].ToString() + "~" + dsResGraph.Tables[0].Rows[row]["iClientId"].ToString()
                    + "~" + dsResGraph.Tables[0].Rows[row]["sClientName"].ToString();
                sData = sData + "~" + dsResGraph.Tables[0].Rows[row]["bCoupon"].ToString() + "~" + dsResGraph.Tables[0].Rows[row]["bCouponRecieved"].ToString() + "~" +
                  dsResGraph.Tables[0].Rows[row]["iRoomStatus"].ToString();
                sData = sData + "~" + dsResGraph.Tables[0].Rows[row]["iFlag"].ToString();
                sData = sData + "~" + dsResGraph.Tables[0].Rows[row]["iBoardBase"].ToString();
                sData = sData + "~" + dsResGraph.Tables[0].Rows[row]["sRemark"].ToString();
                // Entries keep query order within a day, and that position alone decides which
                // Room row shows them, so one order spanning several days can sit in different
                // rows on different days.
                aRoom.Add(sData);
                aItems.SetValue(aRoom, iDaySpan);
            }
            // Number of Room elements to emit: the largest entry count of any day, e.g. counts 2,
            // 0, 5 give 5 rows; with no query rows it stays 0 and no Room is written.
            int iRoomsPerDay = 0;
            for (int day = 0; day < iDays; day++)
            {
                System.Collections.ArrayList aList = (System.Collections.ArrayList)aItems.GetValue(day);
                if ((aList != null) && (aList.Count > iRoomsPerDay)) iRoomsPerDay = aList.Count;
            }

            // Only this parameter and bWeeklyAllwaysFromSunday are read inside try/catch, so a
            // failure there leaves them false, while a failing GetParam for the other flags
            // propagates to the caller.
            bool bEchResGetColor = false;
            try
            {
                // A flag is on only when the parameter text equals "True" exactly; any other
                // value, including a different letter case, counts as off.
                bEchResGetColor = (_mdb.GetParam("bEchResGetColor") == "True");
            }
            catch { }
            bool bCellDblHeight = false;
            bCellDblHeight = (_mdb.GetParam("bRoomBoard_CellDblHeight") == "True");
            bool bShowRoomBoard = (_mdb.GetParam("bShowRoomBoard") == "True");
            bool bOnToday_Show_Yesturday = false;
            bOnToday_Show_Yesturday = (_mdb.GetParam("bOnToday_Show_Yesturday") == "True");
            bool bWeeklyAllwaysFromSunday = false;
            try
            {
                bWeeklyAllwaysFromSunday = (_mdb.GetParam("bWeeklyAllwaysFromSunday") == "True");
            }
            catch { }

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            // The root element holds the setting elements first and the Room elements after them,
            // all as direct children.
            System.Xml.XmlElement oRoot = xmlDoc.CreateElement("NewDataSet");
            xmlDoc.AppendChild(oRoot);

            System.Xml.XmlElement nodeRow;
            nodeRow = xmlDoc.CreateElement("ePeriod");
            // The period mode is written as the enum's integer value, not its name.
            System.Xml.XmlText oText = xmlDoc.CreateTextNode(Convert.ToInt32(_ePeriodMode).ToString());
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("iRoomNameColWidth");
            oText = xmlDoc.CreateTextNode(_RoomCal.iRoomNameColWidth.ToString());
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("iLang");
            oText = xmlDoc.CreateTextNode(_Token.iLang.ToString());
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("bEchResGetColor");
            oText = xmlDoc.CreateTextNode(bEchResGetColor ? "1" : "0");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            // This element and bShowPersonsCount are always written as "1", and bFilterOn below is
            // always "0", whatever the settings.
            nodeRow = xmlDoc.CreateElement("iShowResWithNoLinaLine");
            oText = xmlDoc.CreateTextNode("1");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("bShowPersonsCount");
            oText = xmlDoc.CreateTextNode("1");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("bRoomBoard_CellDblHeight");
            oText = xmlDoc.CreateTextNode(bCellDblHeight ? "1" : "0");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("bShowRoomBoard");
            oText = xmlDoc.CreateTextNode(bShowRoomBoard ? "1" : "0");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("bOnToday_Show_Yesturday");
            oText = xmlDoc.CreateTextNode(bOnToday_Show_Yesturday ? "1" : "0");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("bWeeklyAllwaysFromSunday");
            oText = xmlDoc.CreateTextNode(bWeeklyAllwaysFromSunday ? "1" : "0");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("bShowImgOnMonthly");
            oText = xmlDoc.CreateTextNode((_RoomCal.ShowImgOnMonthly ? "1" : "0"));
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("bFilterOn");
            oText = xmlDoc.CreateTextNode("0");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            // Unlike the flags above, this one is read through the item-specific GetParam overload
            // using _Token.iItemId.
            bool bMarkCleanRooms = (_mdb.GetParam(_Token.iItemId, "bMarkCleanRooms") == "True");
            nodeRow = xmlDoc.CreateElement("bMarkCleanRooms");
            oText = xmlDoc.CreateTextNode(bMarkCleanRooms ? "1" : "0");
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            nodeRow = xmlDoc.CreateElement("dtToday");
            // ToShortDateString formats with the current culture, as do the dtDate values below,
            // so readers of this XML must parse dates in that same culture.
            oText = xmlDoc.CreateTextNode(System.DateTime.Now.ToShortDateString());
            nodeRow.AppendChild(oText);
            oRoot.AppendChild(nodeRow);

            System.Xml.XmlElement nodeRoom;
            System.Xml.XmlElement nodeDay;

            for (int row = 0; row < iRoomsPerDay; row++)
            {
                nodeRoom = xmlDoc.CreateElement("Room");
                oRoot.AppendChild(nodeRoom);

                nodeRow = xmlDoc.CreateElement("iItemId");
                oText = xmlDoc.CreateTextNode(_Token.iItemId.ToString());
                nodeRow.AppendChild(oText);
                nodeRoom.AppendChild(nodeRow);

                // iItemsSort and iSort are fixed at 999 for every one of these rows.
                nodeRow = xmlDoc.CreateElement("iItemsSort");
                oText = xmlDoc.CreateTextNode("999");
                nodeRow.AppendChild(oText);
                nodeRoom.AppendChild(nodeRow);

                nodeRow = xmlDoc.CreateElement("iSubItemId");
                // The sub-item id offsets the item id by one million, e.g. item 42 gives 1000042.
                oText = xmlDoc.CreateTextNode((1000000 + Convert.ToInt32(_Token.iItemId)).ToString());
                nodeRow.AppendChild(oText);
                nodeRoom.AppendChild(nodeRow);

                nodeRow = xmlDoc.CreateElement("sRoomType");
                oText = xmlDoc.CreateTextNode(_mdb.Translate("ResWithNoLina", 
                            _Token.eLang));
                nodeRow.AppendChild(oText);
                nodeRoom.AppendChild(nodeRow);

                nodeRow = xmlDoc.CreateElement("iRoomId");
                // Room ids count up from 999 by row index: row 0 gets 999, row 2 gets 1001.
                oText = xmlDoc.CreateTextNode((999 + row).ToString());
                nodeRow.AppendChild(oText);
                nodeRoom.AppendChild(nodeRow);

                nodeRow = xmlDoc.CreateElement("sName");
                oText = xmlDoc.CreateTextNode("");
                nodeRow.AppendChild(oText);
                nodeRoom.AppendChild(nodeRow);
                
                nodeRow = xmlDoc.CreateElement("iSort");
                oText = xmlDoc.CreateTextNode("999");
                nodeRow.AppendChild(oText);
                nodeRoom.AppendChild(nodeRow);

                nodeRow = xmlDoc.CreateElement("bHide");
                oText = xmlDoc.CreateTextNode("0");
                nodeRow.AppendChild(oText);
                nodeRoom.AppendChild(nodeRow);

                // In week mode the loop starts at slot 1, so the first date of the range gets no
                // Day element and any entries filed in slot 0 are not written.
                for (int day = (_ePeriodMode == ePeriod_t.eWeek) ? 1: 0; day < iDays; day++)
                {
                    nodeDay = xmlDoc.CreateElement("Day");
                    nodeRoom.AppendChild(nodeDay);

                    // The date comes from the slot index, so slot k is always dtStart plus k days,
                    // whatever dates the query rows carried.
                    DateTime dDate = _RoomCal.dtStart.AddDays(day);

                    nodeRow = xmlDoc.CreateElement("dtDate");
                    oText = xmlDoc.CreateTextNode(dDate.ToShortDateString());
                    nodeRow.AppendChild(oText);
                    nodeDay.AppendChild(nodeRow);
                    
                    System.Collections.ArrayList aList = (System.Collections.ArrayList)aItems.GetValue(day);

                    // An occupied Day carries the full record with Vacancy 0; the else branch
                    // writes only six elements with Vacancy 1, so readers must not expect the
                    // occupied fields on vacant days.
                    if ((aList != null) && (aList.Count > row))
                    {
                        string[] aRoom = ((string)aList[row])
                            .Split(Convert.ToChar("~"));

                        nodeRow = xmlDoc.CreateElement("Vacancy");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iItemId");
                        oText = xmlDoc.CreateTextNode(aRoom[0]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iOrderId");
                        oText = xmlDoc.CreateTextNode(aRoom[1]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        // sOrderId keeps exactly the last two characters of the order id: "7"
                        // becomes "07", "12345" becomes "45", and "42" is unchanged.
                        string sOrderId = aRoom[1];
                        if (sOrderId.Length < 2) sOrderId = "0" + sOrderId;
                        else if (sOrderId.Length > 2) sOrderId = sOrderId.Substring(sOrderId.Length - 2);
                        nodeRow = xmlDoc.CreateElement("sOrderId");
                        oText = xmlDoc.CreateTextNode(sOrderId);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iResLineId");
                        // iResLineId, iAdults, iChilds and iInfants are always written as "0" here
                        // rather than taken from the query row.
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("bPaid");
                        oText = xmlDoc.CreateTextNode(aRoom[2]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iClientId");
                        oText = xmlDoc.CreateTextNode(aRoom[3]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("sClientName");
                        oText = xmlDoc.CreateTextNode(aRoom[4]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("bCoupon");
                        oText = xmlDoc.CreateTextNode(aRoom[5]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("bCouponRecieved");
                        oText = xmlDoc.CreateTextNode(aRoom[6]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        // The color index comes from the two-character order id folded into 0..50:
                        // "87" gives 87 − 50 = 37, "50" stays 50, "07" gives 7; Convert.ToInt16
                        // throws if those characters are not numeric.
                        int iColor = Convert.ToInt16(sOrderId);
                        if (iColor > 50) iColor = iColor - 50;
                        nodeRow = xmlDoc.CreateElement("iColor");
                        oText = xmlDoc.CreateTextNode(iColor.ToString());
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iAdults");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iChilds");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iInfants");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iRoomStatus");
                        oText = xmlDoc.CreateTextNode(aRoom[7]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iFlag");
                        oText = xmlDoc.CreateTextNode(aRoom[8]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iBoardBase");
                        oText = xmlDoc.CreateTextNode(aRoom[9]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("sRemark");
                        oText = xmlDoc.CreateTextNode(aRoom[10]);
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);
                    }
                    else
                    {
                        // A vacant slot carries zeros for the ids and bPaid.
                        nodeRow = xmlDoc.CreateElement("Vacancy");
                        oText = xmlDoc.CreateTextNode("1");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iItemId");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iOrderId");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("sOrderId");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("iResLineId");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);

                        nodeRow = xmlDoc.CreateElement("bPaid");
                        oText = xmlDoc.CreateTextNode("0");
                        nodeRow.AppendChild(oText);
                        nodeDay.AppendChild(nodeRow);
                    }
                }
            }
            // OuterXml serializes from the root element; the declaration created above is never
            // appended to the document, so the string does not include it.
            return xmlDoc.OuterXml;
        }
    }
}
