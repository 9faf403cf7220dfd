using System;
using System.Collections.Generic;
using EZCommon;
using EZdb;

namespace EZBrain
{
    /// <summary>The meals that the board bases give (Reservations.iBoardBase: 1 bed and breakfast, 2 half board, 3 full board), in their order of the day.</summary>
    public partial class CMealsTypes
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

        /// <summary>The place of the meal in lstMealsHeader; -1 where there is none.</summary>
        public int GetMealTypeIndex(short iExtraType, short iExtraId)
        {
            return lstMealsHeader.FindIndex(x => x.iExtraType == iExtraType && x.iExtraId == iExtraId);
        }
    }
}
