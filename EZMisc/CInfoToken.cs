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

        // the station's mode, licence and user; the properties it serves; the program's events
        public AppMode eAppMode = AppMode.Server;
        public int iLicenseType;
        public bool bSafeMode;
        public DateTime dtLastRepl_LocalTime = CMisc.dt20000101();
        public eUserPermission_t eUserPermission = eUserPermission_t.NoCancel;
        public int iUserId;
        public int iCurrUserId;
        public List<CItem> lstItems = new List<CItem>();
        public CGeneralEvent GeneralEvent = new CGeneralEvent();

        // the boards: the head office (all properties at once), the station's login property, the language's direction, the tables' cache
        public bool bHeadOffice;
        public bool bHeadOfficeStation;
        public short iLoginItemId;
        public eDir_t eLangDir = eDir_t.HR;
        public BCCash Cash;

        // the online service: the program's version, the language's number, the chain's and the invoices' properties
        public int iVer;
        public short iLang;
        public short iRealParentItemId;
        public short iInvoiceItemId;

        public void AddItem(CItem Item)
        {
            if (GetItem(Item.iItemId) == null)
                lstItems.Add(Item);
        }

        /// <summary>The property iItemId of lstItems; null where the station doesn't serve it.</summary>
        public CItem GetItem(short iItemId)
        {
            return lstItems.Find(x => x.iItemId == iItemId);
        }
    }
}
