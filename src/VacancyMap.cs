/*
 * Builds a day-by-day vacancy grid for the room categories of one item and optional branch, and
 * turns it into XML for a report. Init must run first; it loads sub-items and their named rooms
 * into lists with matching id indexes. Fill then gives every room a zeroed day array over a date
 * range and marks reservations into it. sXML reads those arrays to write one vacancy figure per
 * sub-item and day. Reservations with no room, or with a room not in the list, are counted in the
 * sub-item's Room_0.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml;
using EZdb;
using EZCommon;

/*
 * iItemId, iItemBranchId and SubItem uniquely identify a "Category".
 * 
 * 
 */

namespace MidaLia
{
    public class CVacancyMap
    {
        short _iItemId;
        short _iItemBranchId;
        /// <summary>
        /// lstSubItems and lstSubItems_Index are kept in step, with each sub-item's id stored as a
        /// boxed int at the same position. Lookups must therefore pass an int, because a boxed
        /// short does not equal a boxed int.
        /// </summary>
        ArrayList lstSubItems;
        ArrayList lstSubItems_Index;
        CMdb _mdb;

        /// <summary>
        /// Re-running Init replaces both lists, dropping any filled days. For the room query, a
        /// branch id of 0 or less adds no branch filter.
        /// </summary>
        public void Init(CMdb a_mdb, short a_iItemId, short a_iItemBranchId)
        {
            _mdb = a_mdb;
            _iItemId = a_iItemId;
            _iItemBranchId = a_iItemBranchId;
            lstSubItems = new ArrayList();
            lstSubItems_Index = new ArrayList();

            DataSet ds = _mdb.dsSubItemList(false, _iItemId, _iItemBranchId);
            DataRow dr;
            int iSubItemId;
            CSubItem_VacancyMap SI;
            string sSQL;

            for (int idx = 0; idx < ds.Tables[0].Rows.Count; idx++)
            {
                dr = ds.Tables[0].Rows[idx];
                SI = new CSubItem_VacancyMap();
                SI.iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                SI.sSubItemName = dr["sName"].ToString();
                SI.iRoomsQty = Convert.ToInt16(dr["iQty"]);
                 lstSubItems.Add(SI);
                 lstSubItems_Index.Add(SI.iSubItemId);
            }

            sSQL = "select RN.iSubItemId, RN.iRoomId from tblSIRoomsNames as RN inner join SubItems as SI on RN.iItemId = SI.iItemId and RN.iSubItemId = SI.iSubItemId where RN.iItemId = @iItemId";
            sSQL = sSQL.Replace("@iItemId", _iItemId.ToString());
            if (_iItemBranchId > 0)
                sSQL += " AND SI.iItemBranchId = " + _iItemBranchId.ToString();
            ds = _mdb.ds(sSQL);
            for (int idx = 0; idx < ds.Tables[0].Rows.Count; idx++)
            {
                dr = ds.Tables[0].Rows[idx];
                iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                // A room row whose sub-item is not in the list makes GetSI throw, since IndexOf
                // gives -1.
                SI = GetSI(iSubItemId);

                CRoom_VacancyMap r = new CRoom_VacancyMap();
                r.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                // Room lists exist only for sub-items with at least one named room; elsewhere they
                // stay null, and callers test for that.
                if (SI.lstRooms == null)
                {
                    SI.lstRooms = new ArrayList();
                    SI.lstRooms_Index = new ArrayList();
                }
                    SI.lstRooms.Add(r);
                    SI.lstRooms_Index.Add(r.iRoomId);
            }
        }

        DateTime _dtStart;
        DateTime _dtEnd;

        /// <summary>
        /// iDays is the whole number of days between the bounds, so the end date gets no slot: 1 to
        /// 31 January gives 30 slots, indexes 0 to 29. Every room and Room_0 get a fresh zeroed
        /// array, then each reservation marks the days it covers inside the range. Returns true; a
        /// failure throws instead.
        /// </summary>
        public bool Fill(DateTime a_dtStart, DateTime a_dtEnd)
        {
             _dtStart = a_dtStart;
            _dtEnd = a_dtEnd;
            DataSet ds;
            DataRow dr;
            DateTime dtStart;
            DateTime dtEnd;
            int iSubItemId;
            int index;
            short iRoomId;
            CRoom_VacancyMap r;

            int iDays = (_dtEnd - _dtStart).Days;
            for (int idx = 0; idx < this.lstSubItems.Count; idx++)
            {
                CSubItem_VacancyMap SI = (CSubItem_VacancyMap)this.lstSubItems[idx];
                SI.Room_0.aDays = Array.CreateInstance(typeof(Int32), iDays);
                for (int ctr = 0; ctr < iDays; ctr++)
                    SI.Room_0.aDays.SetValue(0, ctr);
                
                for(int ctr = 0; SI.lstRooms != null && ctr < SI.lstRooms.Count; ctr++)
                {
                    r = (CRoom_VacancyMap)SI.lstRooms[ctr];
                    r.aDays = Array.CreateInstance(typeof(Int32), iDays);
                    for (int ctr0 = 0; ctr0 < iDays; ctr0++)
                        r.aDays.SetValue(0, ctr0);
                }
            }

            ds = dsReservations();
            for (int idx = 0; idx < ds.Tables[0].Rows.Count; idx++)
            {
                dr = ds.Tables[0].Rows[idx];
                dtStart = Convert.ToDateTime(dr["dtStart"]);
                dtEnd = Convert.ToDateTime(dr["dtEnd"]);
                iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                iRoomId = Convert.ToInt16(dr["iRoomId"]);

                r = GetRoom(iSubItemId, iRoomId);
                
                // The walk starts at the later of the reservation start and the range start. It
                // ends at the earlier of the reservation end and the day before the range end,
                // both inclusive. Example with a range of 1 to 31 January: a stay from 30 December
                // to 2 January marks indexes 0 and 1.
                for (DateTime dt = dtStart < _dtStart ? _dtStart : dtStart; dt <= (dtEnd > _dtEnd.AddDays(-1) ? _dtEnd.AddDays(-1) : dtEnd); dt = dt.AddDays(1))
                {
                    index = (dt - _dtStart).Days;
                    // Room id 0 stands for reservations without a named room, so its slot counts
                    // them per day. A named room is simply marked occupied with 1, however many
                    // reservations overlap.
                    if (iRoomId == 0)
                        r.aDays.SetValue(Convert.ToInt32(r.aDays.GetValue(index)) + 1, index);
                    else
                        r.aDays.SetValue(1, index);
                    
                }
            }
            return true;
        }

        /// <summary>
        /// Needs Fill to have run, since each sub-item's Room_0 array gives the number of days to
        /// write. The root holds the report name, the current date and time, and 31 MonthDays
        /// entries numbered 1 to 31. It then holds one SubItem per category with a positive room
        /// count, with that category's days grouped into Month elements.
        /// </summary>
        public string sXML(string sRptName)
        {
            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement xNode, xNode1, xNode2, xNode3;
            XmlElement xMonth = null;
            XmlText xText;
            XmlNode root;

            root = XmlDoc.CreateElement("root");
            XmlDoc.AppendChild(root);

            xNode = XmlDoc.CreateElement("sRptName");
            xText = XmlDoc.CreateTextNode(CStr.ParseXmlCompitible(sRptName));
            xNode.AppendChild(xText);
            root.AppendChild(xNode);

            xNode = XmlDoc.CreateElement("dtNow");
            xText = XmlDoc.CreateTextNode(EZCommon.dt.Now().ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            xNode.AppendChild(xText);
            root.AppendChild(xNode);

            // Fixed column headings 1 to 31, written once whatever the range.
            for (int idx = 1; idx < 32; idx++)
            {
                xNode = XmlDoc.CreateElement("MonthDays");
                root.AppendChild(xNode);
                xNode1 = XmlDoc.CreateElement("Day");
                xText = XmlDoc.CreateTextNode(idx.ToString());
                xNode1.AppendChild(xText);
                xNode.AppendChild(xNode1);
            }

            int iMonth = -1;
            CSubItem_VacancyMap SI;
            DateTime dtDate;
            bool bEven;
            for (int idx = 0; idx < this.lstSubItems.Count; idx++)
            {
                SI = (CSubItem_VacancyMap)this.lstSubItems[idx];
                // Categories with no rooms are left out of the report entirely.
                if (SI.iRoomsQty <= 0)
                    continue;
                xNode = XmlDoc.CreateElement("SubItem");
                root.AppendChild(xNode);
                
                xNode1 = XmlDoc.CreateElement("iSubItemId");
                xText = XmlDoc.CreateTextNode(SI.iSubItemId.ToString());
                xNode1.AppendChild(xText);
                xNode.AppendChild(xNode1);
                
                xNode1 = XmlDoc.CreateElement("sSubItemName");
                xText = XmlDoc.CreateTextNode(SI.sSubItemName);
                xNode1.AppendChild(xText);
                xNode.AppendChild(xNode1);

                int iLoop = SI.Room_0.aDays.Length;
                iMonth = -1;
                for (int ctr = 0; ctr < iLoop; ctr++)
                {
                    dtDate = this._dtStart.AddDays(ctr);
                    // A new Month element opens whenever the calendar month changes. A range from
                    // 20 January to 10 February gives two Month elements, of 12 and 9 days.
                    if (iMonth != dtDate.Month)
                    {
                        iMonth = dtDate.Month;

                        xMonth = XmlDoc.CreateElement("Month");
                        xNode.AppendChild(xMonth);

                        xNode1 = XmlDoc.CreateElement("iMonth");
                        xText = XmlDoc.CreateTextNode(iMonth.ToString());
                        xNode1.AppendChild(xText);
                        xMonth.AppendChild(xNode1);

                        xNode1 = XmlDoc.CreateElement("Year");
                        xText = XmlDoc.CreateTextNode(dtDate.Year.ToString());
                        xNode1.AppendChild(xText);
                        xMonth.AppendChild(xNode1);

                        int i = 0;
                        // bEven is 1 for even month numbers, such as February (2), and 0 for odd
                        // ones.
                        System.Math.DivRem(iMonth, 2, out i);
                        bEven = i == 0;


                        xNode1 = XmlDoc.CreateElement("bEven");
                        xText = XmlDoc.CreateTextNode(bEven == true ? "1" : "0");
                        xNode1.AppendChild(xText);
                        xMonth.AppendChild(xNode1);
                    }

                    xNode1 = XmlDoc.CreateElement("Day");
                    xMonth.AppendChild(xNode1);

                    xNode2 = XmlDoc.CreateElement("dtDate");
                    xText = XmlDoc.CreateTextNode(dtDate.ToShortDateString());
                    xNode2.AppendChild(xText);
                    xNode1.AppendChild(xNode2);

                    xNode2 = XmlDoc.CreateElement("iVacancy");
                    // Vacancy is the room count minus the day's occupancy, summed over named rooms
                    // and Room_0. Example: 10 rooms, with 3 named rooms occupied and a Room_0
                    // count of 2, gives 5. The figure goes below zero when bookings exceed the
                    // count.
                    xText = XmlDoc.CreateTextNode((SI.iRoomsQty - SI.GetiOcc(ctr)).ToString());
                    xNode2.AppendChild(xText);
                    xNode1.AppendChild(xNode2);

                    xNode2 = XmlDoc.CreateElement("bWeekEnd");
                    // Friday and Saturday count as weekend days.
                    xText = XmlDoc.CreateTextNode(dtDate.DayOfWeek == DayOfWeek.Friday || dtDate.DayOfWeek == DayOfWeek.Saturday ? "1" : "0");
                    xNode2.AppendChild(xText);
                    xNode1.AppendChild(xNode2);
                }

            }
            return XmlDoc.OuterXml;
        }

        DataSet dsReservations()
        {
            string sSQL;
            sSQL = _mdb.SQLQuery("Misc");
            sSQL = sSQL.Split(Convert.ToChar("~"))[12];
            sSQL = sSQL.Replace("@bHeadOffice", "0");
            sSQL = sSQL.Replace("@iItemId", _iItemId.ToString());
            sSQL = sSQL.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", _dtEnd.ToString("yyyy-MM-dd"));
            if (_iItemBranchId > 0)
                sSQL += " AND SI.iItemBranchId = " + _iItemBranchId.ToString();
            return _mdb.ds(sSQL);
        }


        /// <summary>
        /// An id not in the list gives index -1, and the indexer throws.
        /// </summary>
        CSubItem_VacancyMap GetSI(int iSubItemId)
        {
            int index = lstSubItems_Index.IndexOf(iSubItemId);
            return (CSubItem_VacancyMap)lstSubItems[index];
        }

        CRoom_VacancyMap GetRoom(int iSubItemId, short iRoomId)
        {
            CSubItem_VacancyMap SI = GetSI(iSubItemId);
            if(iRoomId > 0)
                return GetRoom(SI, iRoomId);
            else
                return SI.Room_0;
        }

        /// <summary>
        /// Falls back to Room_0 for a room id of 0 or less. The catch also returns Room_0 for an id
        /// not in the list or a sub-item with no room list.
        /// </summary>
        CRoom_VacancyMap GetRoom(CSubItem_VacancyMap SI, short iRoomId)
        {
            try
            {
                if (iRoomId > 0)
                {
                    int index = SI.lstRooms_Index.IndexOf(iRoomId);
                    return (CRoom_VacancyMap)SI.lstRooms[index];
                }
                else
                    return SI.Room_0;
            }
            catch
            {
                return SI.Room_0;
            }

        }
    }
    
    /// <summary>
    /// One room's occupancy for each day of the filled range; aDays holds Int32 values and is null
    /// until Fill runs.
    /// </summary>
    public class CRoom_VacancyMap
    {
        public short iRoomId = 0;
        public Array aDays;

        public int GetiOcc(int iIndex)
        {
            return Convert.ToInt32(aDays.GetValue(iIndex));
        }
    }

    public class CSubItem_VacancyMap
    {
        public int iSubItemId = 0;
        public string sSubItemName;
        public short iRoomsQty = 0;
        public ArrayList lstRooms;
        public ArrayList lstRooms_Index;
        /// <summary>
        /// Collects reservations with no named room; it is created along with the sub-item.
        /// </summary>
        public CRoom_VacancyMap Room_0 = new CRoom_VacancyMap();

        /// <summary>
        /// Adds the day's value from each named room and from Room_0; the index must be within the
        /// filled range.
        /// </summary>
        public int GetiOcc(int iIndex)
        {
            int iToRet = 0;
            for (int ctr = 0; lstRooms != null && ctr < lstRooms.Count; ctr++)
                iToRet += Convert.ToInt32(((CRoom_VacancyMap)(lstRooms[ctr])).aDays.GetValue(iIndex));

            iToRet += Convert.ToInt32(this.Room_0.aDays.GetValue(iIndex));

            return iToRet;
        }
    }

}
