/*
 * Loads a property's departments, extras and cleaning kinds from the local database when it is
 * constructed. The parent property is passed to the department and extras lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EZBrain;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>What the cash register of a property keeps at hand: its departments, its extras and its cleaning kinds (CleanTypes, by iCleanId).</summary>
    public class CItemCashRepo
    {
        public CDeptsList DeptsList;
        public CExtrasList ExtrasList;
        public Dictionary<short, CClean> lstCleanings = new Dictionary<short, CClean>();

        public CItemCashRepo(CInfoToken Token, CMdb mdb, short iItemId, short iParentItemId)
        {
            DeptsList = new CDeptsList(Token);
            DeptsList.LoadFromDB(iItemId, iParentItemId, mdb, Token.eLang);
            ExtrasList = new CExtrasList(new CDBInterface(mdb), iItemId, iParentItemId, Token.eLang);
            // Cleaning kinds are read for iItemId only, never for its parent. A null DataSet
            // leaves lstCleanings empty.
            DataSet ds = mdb.ds("SELECT iCleanId, sDesc, sShortDesc FROM CleanTypes WHERE iItemId = " + iItemId.ToString() + " ORDER BY iCleanId");
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                CClean Clean = new CClean();
                Clean.iCleanId = Convert.ToInt16(ds.Tables[0].Rows[i]["iCleanId"]);
                Clean.sDesc = Convert.ToString(ds.Tables[0].Rows[i]["sDesc"]);
                Clean.sShortDesc = Convert.ToString(ds.Tables[0].Rows[i]["sShortDesc"]);
                // Assigning by key means a repeated iCleanId keeps the last row read, whereas Add
                // would throw on it.
                lstCleanings[Clean.iCleanId] = Clean;
            }
        }
    }
}
