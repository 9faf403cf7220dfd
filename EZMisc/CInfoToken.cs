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

        // the boards: the station's mode and properties, the head office (all properties at once), the language's direction, the tables' cache
        public AppMode eAppMode = AppMode.OffLine;
        public bool bHeadOffice;
        public bool bHeadOfficeStation;
        public short iLoginItemId;
        public eDir_t eLangDir = eDir_t.HR;
        public List<CItem> lstItems = new List<CItem>();
        public BCCash Cash;

        /// <summary>The station's property (item) of that number; null where the station has none.</summary>
        public CItem GetItem(short iItemId)
        {
            return lstItems.Find(x => x.iItemId == iItemId);
        }
    }
}
