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

        // the language of the station; the property that issues its invoices
        public short iRealParentItemId;
        public short iInvoiceItemId;
        public short iLang;

        /// <summary>The station's own property (iItemId) of lstItems.</summary>
        public CItem Item
        {
            get { return GetItem(iItemId); }
        }

        /// <summary>The property iItemId of lstItems; null where the station doesn't serve it.</summary>
        public CItem GetItem(short iItemId)
        {
            return lstItems.Find(x => x.iItemId == iItemId);
        }

        // the currencies (0 NIS, 1 USD, 2 EURO, 3 GBP): the country's own, the exchange rate of each to it, their symbols
        public short iCountryCurrency = 0;
        public Array aExchangeRates = new decimal[] { 1, 1, 1, 1 };
        private string[] _asCurrencySymbol = new string[] { "\u20aa", "$", "\u20ac", "\u00a3" };

        public string sCurrencySymbol
        {
            get { return GetCurrencySymbol(iCountryCurrency); }
        }

        public string GetCurrencySymbol(short iCurrency)
        {
            return iCurrency >= 0 && iCurrency < _asCurrencySymbol.Length ? _asCurrencySymbol[iCurrency] : "";
        }
    }
}
