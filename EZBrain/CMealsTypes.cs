using System;
using System.Collections.Generic;
using EZCommon;
using EZdb;

namespace EZBrain
{
    /// <summary>The meals that the board bases give (Reservations.iBoardBase: 3 bed and breakfast, 11 half board, 15 full board), in their order of the day.</summary>
    public class CMealsTypes
    {
        public class CMealHeader
        {
            public short iExtraType;
            public short iExtraId;
            public string sDesc = "";
            // the day's totals of the meal, as the rooms board sums its rooms
            public int iTotalAdults;
            public int iTotalChilds;
        }

        public const short Breakfast = 1, Lunch = 2, Dinner = 3;

        public List<CMealHeader> lstMealsHeader = new List<CMealHeader>();

        public void Fill(short iItemId, CDBInterface DBInterface, eLang_t eLang, DateTime dtDate)
        {
            lstMealsHeader.Clear();
            foreach (short iMeal in new short[] { Breakfast, Lunch, Dinner })
                lstMealsHeader.Add(new CMealHeader { iExtraType = iMeal, sDesc = DBInterface.mdb.Translate(iMeal == Breakfast ? "Breakfast" : iMeal == Lunch ? "Lunch" : "Dinner", eLang) });
        }

        /// <summary>
        /// The meals of the board, then, for the kitchen's reports (eRpt), each meal that the property sells as an extra
        /// (ItemExtrasPriceList of kind 1 breakfast, 2 lunch, 3 dinner) in a column of its own.
        /// </summary>
        public void Fill(short iItemId, CDBInterface DBInterface, eLang_t eLang, DateTime dtDate, eRpt_t eRpt)
        {
            Fill(iItemId, DBInterface, eLang, dtDate);
            System.Data.DataSet ds = DBInterface.mdb.ds("SELECT iExtraType, iExtraId, isnull(sDesc, '') AS sDesc FROM ItemExtrasPriceList WHERE iItemId = " + iItemId.ToString() +
                " AND iExtraType IN (1, 2, 3) AND isnull(bActive, 1) = 1 ORDER BY iExtraType, iExtraId");
            if (ds == null)
                return;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                lstMealsHeader.Add(new CMealHeader { iExtraType = Convert.ToInt16(dr["iExtraType"]), iExtraId = Convert.ToInt16(dr["iExtraId"]), sDesc = dr["sDesc"].ToString() });
        }

        /// <summary>The place of the meal in lstMealsHeader; -1 where there is none.</summary>
        public int GetMealTypeIndex(short iExtraType, short iExtraId)
        {
            return lstMealsHeader.FindIndex(x => x.iExtraType == iExtraType && x.iExtraId == iExtraId);
        }
    }
}
