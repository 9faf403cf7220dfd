using System;
using System.Collections.Generic;
using EZCommon;

namespace EZMisc
{
    /// <summary>
    /// What the whole program shares about this station: its paths, its property (item), its language and its dictionary.
    /// </summary>
    public class CInfoToken
    {
        public string sDataDir = "";
        public string sMdbPath = "";
        public string sQueriesDir = "";

        public short iItemId;
        public short iParentItemId;

        public eLang_t eLang = eLang_t.Heb;
        public EZResMgr.CDictionary Dictionary;

        // the online service: the mode, the program's version and the properties (items) of the station
        public AppMode eAppMode = AppMode.OffLine;
        public int iVer;
        public short iLang;
        public short iRealParentItemId;
        public short iInvoiceItemId;
        public bool bHeadOfficeStation;
        public List<CItem> lstItems = new List<CItem>();
        public DateTime dtLastRepl_LocalTime;

        public void AddItem(CItem Item)
        {
            if (GetItem(Item.iItemId) == null)
                lstItems.Add(Item);
        }

        /// <summary>The station's property (item) of that number; null where the station has none.</summary>
        public CItem GetItem(short iItemId)
        {
            return lstItems.Find(x => x.iItemId == iItemId);
        }
    }
}
