/*
 * Builds a day-by-day dining room report in three calls that share aDates and MealsTyps. Init sets
 * the period, fills the meal headers and creates one empty node per day. Fill reads the
 * reservation lines and adds a line with diner counts per meal to each day on which a line dines.
 * GetXml then writes the headers and the days. Fill adds to the day lists that Init created
 * without clearing them, so Init comes before each fresh Fill.
 */
using System;
using System.Data;
using System.Xml;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>
    /// The dining room over a period: day by day, each room's diners at each meal. A reservation line dines by its board base
    /// (Reservations.iBoardBase, the bits of its meals as the rooms board reads them: 2 breakfast, 4 lunch, 8 dinner; 3 bed and breakfast,
    /// 11 half board, 15 full board), its nights being dtStart to dtEnd: breakfast on the mornings after its nights, dinner on the evenings
    /// of its nights, lunch on its whole days; its adults and children dine, infants are counted apart.
    /// </summary>
    public class CDinningRoomRpt2
    {
        private CDBInterface _DBInterface;
        private short _iItemId;
        private eLang_t _eLang;
        private eDinningRoomGroupBy_t _eGroupBy;
        private DateTime _dtStart;
        private DateTime _dtEnd;

        public CMealsTypes MealsTyps = new CMealsTypes();
        /// <summary>A CDinningRoomRpt_DateNode a day of the period.</summary>
        public Array aDates;

        public CDinningRoomRpt2(CDBInterface a_DBInterface)
        {
            _DBInterface = a_DBInterface;
        }

        public void Init(short iItemId, eLang_t eLang, eDinningRoomGroupBy_t eGroupBy, DateTime dtStart, DateTime dtEnd)
        {
            _iItemId = iItemId;
            _eLang = eLang;
            _eGroupBy = eGroupBy;
            _dtStart = dtStart.Date;
            // The end is exclusive, and an end on or before the start gives one day: Monday to
            // Monday covers Monday only, and Monday to Thursday covers Monday, Tuesday and
            // Wednesday.
            _dtEnd = dtEnd.Date > dtStart.Date ? dtEnd.Date : dtStart.Date.AddDays(1);
            // The headers are the three board meals only, at index 0 breakfast, 1 lunch and 2
            // dinner, each with iExtraId 0, which is what Fill looks up.
            MealsTyps.Fill(iItemId, _DBInterface, eLang, _dtStart);
            aDates = Array.CreateInstance(typeof(CDinningRoomRpt_DateNode), (_dtEnd - _dtStart).Days);
            for (int i = 0; i < aDates.Length; i++)
                aDates.SetValue(new CDinningRoomRpt_DateNode { dtDate = _dtStart.AddDays(i) }, i);
        }

        public bool Fill()
        {
            return Fill(false, 0, false, 0, "");
        }

        /// <summary>The meals of the active lines of the property (bByOrder: of order iOrderId only) in the period.</summary>
        public bool Fill(bool bByOrder, int iOrderId, bool bByRoom, int iRoomId, string sRptName)
        {
            try
            {
                // Lines are taken from one day before the period, because a line whose last night
                // is the eve of the first day still has breakfast on the first morning. Lines
                // without a board base are left out.
                DataSet ds = _DBInterface.mdb.ds("SELECT R.iItemId, R.iLineId, R.iOrderId, R.iRoomId, R.dtStart, R.dtEnd, isnull(R.iBoardBase, 0) AS iBoardBase, " +
                    "isnull(R.iAdults, 0) AS iAdults, isnull(R.iChilds, 0) AS iChilds, isnull(R.iInfants, 0) AS iInfants, isnull(C.sFullName, '') AS sClientName " +
                    "FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId LEFT JOIN Clients C ON C.iClientId = O.iClientId " +
                    "WHERE R.iItemId = " + _iItemId.ToString() + " AND R.iLineType = 0 AND R.iStatus <> 0 AND O.iStatus <> 0 AND isnull(R.iBoardBase, 0) > 0 " +
                    (bByOrder ? "AND R.iOrderId = " + iOrderId.ToString() + " " : "") + (bByRoom ? "AND R.iRoomId = " + iRoomId.ToString() + " " : "") +
                    "AND R.dtStart <= '" + _dtEnd.ToString("yyyy-MM-dd") + "' AND R.dtEnd >= '" + _dtStart.AddDays(-1).ToString("yyyy-MM-dd") + "' ORDER BY R.iRoomId");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // dtOut is the departure day, the day after the last night.
                    DateTime dtIn = Convert.ToDateTime(dr["dtStart"]).Date, dtOut = Convert.ToDateTime(dr["dtEnd"]).Date.AddDays(1);
                    int iBoardBase = Convert.ToInt32(dr["iBoardBase"]);
                    foreach (CDinningRoomRpt_DateNode oDay in aDates)
                    {
                        CDinningRoomRpt2_Line oLine = null;
                        foreach (short iMeal in new short[] { CMealsTypes.Breakfast, CMealsTypes.Lunch, CMealsTypes.Dinner })
                        {
                            // Nights Monday and Tuesday (dtStart Monday, dtEnd Tuesday, dtOut
                            // Wednesday) with board 15 give dinner Monday and Tuesday, breakfast
                            // Tuesday and Wednesday, and lunch Tuesday only. With 11, which lacks
                            // bit 4, there is no lunch.
                            bool bDines = iMeal == CMealsTypes.Breakfast ? (iBoardBase & 2) != 0 && oDay.dtDate > dtIn && oDay.dtDate <= dtOut
                                        : iMeal == CMealsTypes.Dinner ? (iBoardBase & 8) != 0 && oDay.dtDate >= dtIn && oDay.dtDate < dtOut
                                        : (iBoardBase & 4) != 0 && oDay.dtDate > dtIn && oDay.dtDate < dtOut;
                            if (!bDines) continue;
                            // A line is created only on a day where at least one of its meals
                            // falls, so a day without meals gets no room entry for it. Each
                            // reservation line gets its own entry on each day.
                            if (oLine == null)
                            {
                                oLine = new CDinningRoomRpt2_Line { iItemId = Convert.ToInt16(dr["iItemId"]), iOrderId = Convert.ToInt32(dr["iOrderId"]),
                                    iReservationLineId = Convert.ToInt32(dr["iLineId"]), iRoomId = dr["iRoomId"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iRoomId"]),
                                    sClientName = dr["sClientName"].ToString(), aaMeals = new CRoomMeal[MealsTyps.lstMealsHeader.Count] };
                                // Every slot gets an object, so the meals the line does not eat
                                // still show zero counts.
                                for (int i = 0; i < oLine.aaMeals.Length; i++) oLine.aaMeals[i] = new CRoomMeal();
                                oDay.lstValues.Add(oLine);
                            }
                            // Each meal slot gets its line's counts once, so a slot holds the
                            // adults, children and infants of that one reservation line.
                            CRoomMeal oMeal = oLine.aaMeals[MealsTyps.GetMealTypeIndex(iMeal, 0)];
                            oMeal.iAdults += Convert.ToInt32(dr["iAdults"]);
                            oMeal.iChilds += Convert.ToInt32(dr["iChilds"]);
                            oMeal.iInfants += Convert.ToInt32(dr["iInfants"]);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // On an error the days keep whatever lines were added before it.
                CLogger.LogErr("CDinningRoomRpt2.Fill", ex);
                return false;
            }
        }

        /// <summary>MealsList (the meals' names), then a DayDevide a day: its date and a Room each with its Meals (iAdults, iChilds, iInfants of each meal).</summary>
        public string GetXml(string sRptName, eLang_t eLang)
        {
            // The day elements follow aDates, so a day without rooms still gets a DayDevide
            // holding only its date. Each room's Meal elements follow the header order and match
            // MealsList by position.
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("NewDataSet");
            doc.AppendChild(root);
            XmlElement elList = doc.CreateElement("MealsList");
            root.AppendChild(elList);
            foreach (CMealsTypes.CMealHeader oHeader in MealsTyps.lstMealsHeader)
                Add(doc, Add(doc, elList, "Meal", null), "sDesc", oHeader.sDesc);
            foreach (CDinningRoomRpt_DateNode oDay in aDates)
            {
                XmlElement elDay = Add(doc, root, "DayDevide", null);
                Add(doc, elDay, "dtDate", oDay.dtDate.ToString("yyyy-MM-dd"));
                foreach (CDinningRoomRpt2_Line oLine in oDay.lstValues)
                {
                    XmlElement elRoom = Add(doc, elDay, "Room", null);
                    Add(doc, elRoom, "iRoomId", oLine.iRoomId.ToString());
                    Add(doc, elRoom, "sClientName", oLine.sClientName);
                    XmlElement elMeals = Add(doc, elRoom, "Meals", null);
                    foreach (CRoomMeal oMeal in oLine.aaMeals)
                    {
                        XmlElement elMeal = Add(doc, elMeals, "Meal", null);
                        Add(doc, elMeal, "iAdults", oMeal.iAdults.ToString());
                        Add(doc, elMeal, "iChilds", oMeal.iChilds.ToString());
                        Add(doc, elMeal, "iInfants", oMeal.iInfants.ToString());
                    }
                }
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// A null value gives an element with no text, used for the container elements. The element
        /// is returned so calls can nest, as in the MealsList loop.
        /// </summary>
        private static XmlElement Add(XmlDocument doc, XmlElement parent, string sName, string sValue)
        {
            XmlElement el = doc.CreateElement(sName);
            if (sValue != null) el.AppendChild(doc.CreateTextNode(sValue));
            parent.AppendChild(el);
            return el;
        }
    }
}
