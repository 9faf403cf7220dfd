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

        // the invoicing property, the country's currency and the slip printers (the cash register)
        public short iInvoiceItemId;
        public short iCountryCurrency;
        public BCPrintSettings PrintSettings;

        /// <summary>The station's own property (iItemId) of lstItems; a bare one where the list lacks it.</summary>
        public CItem Item
        {
            get { return GetItem(iItemId) ?? new CItem { iItemId = iItemId, iParentItemId = iParentItemId, iInvoiceItemId = iInvoiceItemId }; }
        }

        /// <summary>The property iItemId of lstItems; null where the station doesn't serve it.</summary>
        public CItem GetItem(short iItemId)
        {
            return lstItems.Find(x => x.iItemId == iItemId);
        }

        /// <summary>The program's own currencies, as its slips name them: 0 the shekel, 1 the dollar, 2 the euro.</summary>
        public string GetCurrencySymbol(short iCurrency)
        {
            switch (iCurrency)
            {
                case 0: return "\u20AA";
                case 1: return "$";
                case 2: return "\u20AC";
                default: return "";
            }
        }

        public string GetCurrencyShortDesc(short iCurrency)
        {
            switch (iCurrency)
            {
                case 0: return "ILS";
                case 1: return "USD";
                case 2: return "EUR";
                default: return "";
            }
        }
    }
}
