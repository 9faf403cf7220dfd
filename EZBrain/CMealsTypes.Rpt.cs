using System;
using System.Data;
using EZCommon;
using EZdb;

namespace EZBrain
{
    public partial class CMealsTypes
    {
        /// <summary>
        /// The meals for a report: by meal (eRpt_t.CMealsTypes: breakfast, lunch, dinner); by product (eRpt_t.Product, the rooms board's
        /// meals) also each meal extra of the property (ItemExtrasPriceList of kind 1 breakfast, 2 lunch, 3 dinner), after the meals.
        /// </summary>
        public void Fill(short iItemId, CDBInterface DBInterface, eLang_t eLang, DateTime dtDate, eRpt_t eRpt)
        {
            Fill(iItemId, DBInterface, eLang, dtDate);
            if (eRpt != eRpt_t.Product)
                return;
            DataSet ds = DBInterface.mdb.ds("SELECT iExtraType, iExtraId, sDesc FROM ItemExtrasPriceList WHERE iItemId = " + iItemId.ToString()
                + " AND iExtraType IN (" + Breakfast.ToString() + ", " + Lunch.ToString() + ", " + Dinner.ToString() + ") AND isnull(bActive, 1) = 1 ORDER BY iExtraType, iExtraId");
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = ds.Tables[0].Rows[i];
                lstMealsHeader.Add(new CMealHeader { iExtraType = Convert.ToInt16(dr["iExtraType"]), iExtraId = Convert.ToInt16(dr["iExtraId"]), sDesc = dr["sDesc"].ToString() });
            }
        }
    }
}
