/*
 * Computes occupancy for a period whose end is exclusive. Fill builds one night record per day per
 * room type from the SubItems quantities, then walks each active reservation line night by night
 * to count taken rooms and guests. The GetXml methods group those records by room type, month,
 * weekday or day of a month, and write one Table per group plus a Total, each with sums and an
 * occupancy percent. Fill has to run first; the GetXml methods only read _lstNights and
 * _lstSubItems.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>
    /// The occupancy of a property (or of its branch) night by night: the rooms of each room type (SubItems.iQty), the rooms
    /// that active reservation lines take (a line takes the nights dtStart to dtEnd, its last night) and their guests; then shown
    /// by room type, by month, by day of the week or day by day. The occupancy is the rooms taken of the rooms there are.
    /// </summary>
    public class COccRpts
    {
        /// <summary>
        /// One room type on one night: the rooms it has, the reservation lines taking it, and their
        /// guests.
        /// </summary>
        private class CNight
        {
            public DateTime dtDate;
            public int iSubItemId;
            public int iRooms;
            public int iOccupied;
            public int iGuests;
        }

        private CDBInterface _DBInterface;
        private eLang_t _eLang;
        private string _sRptName;
        private short _iItemId;
        private short _iItemBranchId;
        private DateTime _dtStart;
        private DateTime _dtEnd;
        private List<CNight> _lstNights = new List<CNight>();
        private Dictionary<int, string> _lstSubItems = new Dictionary<int, string>();

        /// <summary>
        /// When set, Fill reads every property instead of one, so room types of different
        /// properties that share an id are merged.
        /// </summary>
        public bool HeadOffice;

        public COccRpts(CDBInterface a_DBInterface, eLang_t eLang, string sRptName, short iItemId, short iItemBranchId, DateTime dtStart, DateTime dtEnd)
        {
            _DBInterface = a_DBInterface;
            _eLang = eLang;
            _sRptName = sRptName;
            _iItemId = iItemId;
            _iItemBranchId = iItemBranchId;
            _dtStart = dtStart.Date;
            _dtEnd = dtEnd.Date;
        }

        /// <summary>The month iMonth of iYear.</summary>
        public COccRpts(CDBInterface a_DBInterface, eLang_t eLang, string sRptName, short iItemId, short iItemBranchId, int iYear, int iMonth)
            : this(a_DBInterface, eLang, sRptName, iItemId, iItemBranchId, new DateTime(iYear, iMonth, 1), new DateTime(iYear, iMonth, 1).AddMonths(1))
        {
        }

        /// <summary>Counts each night of the period for each room type (bAll: also the room types that have no room).</summary>
        public bool Fill(bool bAll)
        {
            _lstNights.Clear();
            _lstSubItems.Clear();
            try
            {
                CMdb mdb = _DBInterface.mdb;
                // A branch id above zero is used in place of the property id.
                string sItem = HeadOffice ? "1 = 1" : "iItemId = " + (_iItemBranchId > 0 ? _iItemBranchId : _iItemId).ToString();
                DataSet ds = mdb.ds("SELECT iSubItemId, isnull(sName, sDesc) AS sName, isnull(iQty, 0) AS iQty FROM SubItems WHERE " + sItem +
                    (bAll ? "" : " AND iQty > 0") + " ORDER BY iSort, iSubItemId");
                Dictionary<int, int> lstQty = new Dictionary<int, int>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                    // Quantities of rows sharing an id are summed and the last row's name is kept:
                    // id 3 read with 10 and then 5 rooms gives one type of 15 rooms.
                    lstQty[iSubItemId] = (lstQty.ContainsKey(iSubItemId) ? lstQty[iSubItemId] : 0) + Convert.ToInt32(dr["iQty"]);
                    _lstSubItems[iSubItemId] = dr["sName"].ToString();
                }
                Dictionary<string, CNight> lstByKey = new Dictionary<string, CNight>();
                // With bAll, room types with no rooms still get nights with iRooms 0, so their
                // taken nights are counted but their percent shows 0.
                for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddDays(1))
                    foreach (KeyValuePair<int, int> kv in lstQty)
                    {
                        CNight oNight = new CNight { dtDate = dt, iSubItemId = kv.Key, iRooms = kv.Value };
                        _lstNights.Add(oNight);
                        lstByKey[dt.ToString("yyyyMMdd") + "~" + kv.Key.ToString()] = oNight;
                    }
                // Guests are adults plus children; infants are not counted. The Replace points the
                // property filter at R and leaves the head office's "1 = 1" as it is.
                ds = mdb.ds("SELECT R.iSubItemId, R.dtStart, R.dtEnd, isnull(R.iAdults, 0) + isnull(R.iChilds, 0) AS iGuests " +
                    "FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId " +
                    "WHERE " + sItem.Replace("iItemId", "R.iItemId") + " AND R.iLineType = 0 AND R.iStatus <> 0 AND O.iStatus <> 0 " +
                    "AND R.dtStart < '" + _dtEnd.ToString("yyyy-MM-dd") + "' AND R.dtEnd >= '" + _dtStart.ToString("yyyy-MM-dd") + "'");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // dtEnd is the last night, so a line from Monday to Wednesday takes the nights
                    // Monday, Tuesday and Wednesday. Nights outside the period, or of room types
                    // not read, find no key and are skipped.
                    DateTime dtLineEnd = Convert.ToDateTime(dr["dtEnd"]).Date.AddDays(1);
                    for (DateTime dt = Convert.ToDateTime(dr["dtStart"]).Date; dt < dtLineEnd; dt = dt.AddDays(1))
                    {
                        CNight oNight;
                        if (!lstByKey.TryGetValue(dt.ToString("yyyyMMdd") + "~" + dr["iSubItemId"].ToString(), out oNight)) continue;
                        // Each line adds one taken room per night whatever its guests, so two
                        // lines of one type on one night count two rooms.
                        oNight.iOccupied++;
                        oNight.iGuests += Convert.ToInt32(dr["iGuests"]);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // On an error the lists keep what was built before it.
                CLogger.LogErr("COccRpts.Fill", ex);
                return false;
            }
        }

        public string GetXml_ByRoomType(bool bAll)
        {
            Dictionary<string, List<CNight>> lst = new Dictionary<string, List<CNight>>();
            foreach (KeyValuePair<int, string> kv in _lstSubItems)
                lst[kv.Key.ToString()] = _lstNights.FindAll(x => x.iSubItemId == kv.Key);
            return GetXml(lst, "iSubItemId", k => _lstSubItems[Convert.ToInt32(k)]);
        }

        public string GetXml_ByMonth()
        {
            return GetXml(Group(x => x.dtDate.ToString("yyyy-MM")), "sMonth", k => k);
        }

        /// <summary>
        /// All seven weekdays, 0 Sunday to 6 Saturday as DayOfWeek numbers them, get a Table with
        /// zero sums even when the period has none of that day. The names come from the invariant
        /// culture.
        /// </summary>
        public string GetXml_WeekDays()
        {
            Dictionary<string, List<CNight>> lst = new Dictionary<string, List<CNight>>();
            for (int iDay = 0; iDay < 7; iDay++)
                lst[iDay.ToString()] = _lstNights.FindAll(x => (int)x.dtDate.DayOfWeek == iDay);
            return GetXml(lst, "iWeekDay", k => CultureInfo.InvariantCulture.DateTimeFormat.GetDayName((DayOfWeek)Convert.ToInt32(k)));
        }

        public string GetXmlDaily(int iYear, int iMonth)
        {
            // Nights outside the month get a null key, which Group drops.
            return GetXml(Group(x => x.dtDate.Year == iYear && x.dtDate.Month == iMonth ? x.dtDate.ToString("yyyy-MM-dd") : null), "dtDate", k => k);
        }

        private Dictionary<string, List<CNight>> Group(Func<CNight, string> fnKey)
        {
            Dictionary<string, List<CNight>> lst = new Dictionary<string, List<CNight>>();
            foreach (CNight oNight in _lstNights)
            {
                string sKey = fnKey(oNight);
                if (sKey == null) continue;
                if (!lst.ContainsKey(sKey)) lst[sKey] = new List<CNight>();
                lst[sKey].Add(oNight);
            }
            return lst;
        }

        /// <summary>A Table a group (its key, its name, rooms, rooms taken, guests, percent) and the Total.</summary>
        private string GetXml(Dictionary<string, List<CNight>> lst, string sKeyName, Func<string, string> fnName)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("NewDataSet");
            doc.AppendChild(root);
            Add(doc, root, "sRptName", _sRptName);
            Add(doc, root, "iLang", ((int)_eLang).ToString());
            Add(doc, root, "dtStart", _dtStart.ToShortDateString());
            // _dtEnd is exclusive, so the last day shown is the day before it.
            Add(doc, root, "dtEnd", _dtEnd.AddDays(-1).ToShortDateString());
            foreach (KeyValuePair<string, List<CNight>> kv in lst)
                AddLine(doc, root, "Table", sKeyName, kv.Key, fnName(kv.Key), kv.Value);
            // The Total sums every night Fill built, not only the grouped ones, so in GetXmlDaily
            // it covers the whole period while the Tables cover one month.
            AddLine(doc, root, "Total", sKeyName, "", "", _lstNights);
            return doc.OuterXml;
        }

        private static void AddLine(XmlDocument doc, XmlElement root, string sElement, string sKeyName, string sKey, string sName, List<CNight> lst)
        {
            int iRooms = 0, iOccupied = 0, iGuests = 0;
            foreach (CNight oNight in lst)
            {
                iRooms += oNight.iRooms;
                iOccupied += oNight.iOccupied;
                iGuests += oNight.iGuests;
            }
            XmlElement el = doc.CreateElement(sElement);
            root.AppendChild(el);
            Add(doc, el, sKeyName, sKey);
            Add(doc, el, "sName", sName);
            Add(doc, el, "iRooms", iRooms.ToString());
            Add(doc, el, "iOccupied", iOccupied.ToString());
            Add(doc, el, "iGuests", iGuests.ToString());
            // Rooms taken over rooms, times 100, rounded to two places: 45 of 60 gives 75 and 1 of
            // 3 gives 33.33. No rooms gives 0, and more lines than rooms gives above 100. The
            // invariant culture keeps the decimal point a dot.
            Add(doc, el, "cOccPercent", (iRooms == 0 ? 0 : Math.Round(100m * iOccupied / iRooms, 2)).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A null value is written as empty text, so every field element exists.
        /// </summary>
        private static void Add(XmlDocument doc, XmlElement parent, string sName, string sValue)
        {
            XmlElement el = doc.CreateElement(sName);
            el.AppendChild(doc.CreateTextNode(sValue ?? ""));
            parent.AppendChild(el);
        }
    }
}
