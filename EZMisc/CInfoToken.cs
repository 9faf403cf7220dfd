using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;

namespace EZMisc
{
    /// <summary>
    /// What the whole program shares about this station: its paths, its property (item), its language and its dictionary.
    /// </summary>
    public class CInfoToken
    {
        public string sDataDir = "";
        /// <summary>The station's database: EZData.sdf in the data directory (CMisc's backup keeps it as Backup\EZData.sdf), unless set.</summary>
        public string sMdbPath
        {
            get { return _sMdbPath.Length > 0 ? _sMdbPath : sDataDir + "EZData.sdf"; }
            set { _sMdbPath = value ?? ""; }
        }
        private string _sMdbPath = "";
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
        public short iItemBranchId;
        public short iRealParentItemId;
        public short iInvoiceItemId;
        public EZdb.CCashRipo CashRipo;

        // the boards: the head office (all properties at once), the station's login property, the language's direction, the tables' cache
        public bool bHeadOffice;
        public bool bHeadOfficeStation;
        public eHeadOffice_t eHeadOfficeType;
        public short iLoginItemId;
        public eDir_t eLangDir = eDir_t.HR;
        public BCCash Cash;

        // the online service: the program's version
        public int iVer;

        // the mails: the pictures' folder (beside the program); the property whose mail settings (Params) the station sends with
        public string sImagesDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images") + System.IO.Path.DirectorySeparatorChar;
        public short iMailItemId
        {
            get { CItem oItem = GetItem(iItemId); return oItem != null && oItem.iMailItemId > 0 ? oItem.iMailItemId : iItemId; }
        }

        // the bookkeeping export's parameter files (Scripts beside the program)
        public string sScriptsDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts") + System.IO.Path.DirectorySeparatorChar;

        // the scheduler: when the program started, the replication's thread and switch, the screens that hold it back, the user's last click
        public DateTime dtStartSystem = DateTime.Now;
        public System.Threading.Thread ReplThread;
        public bool bReplEnabled;
        public bool bCashRegOpen;
        public bool bRestaurantOpen;
        public bool bAirPortBoardOpen;
        public bool bIsOpen_ActivityTiming;
        public bool bNeedSuspendStation;
        public DateTime dtLastSystemClicked = DateTime.Now;

        public void MarkSystemClicked()
        {
            dtLastSystemClicked = DateTime.Now;
            bNeedSuspendStation = false;
        }

        public void AddItem(CItem Item)
        {
            if (GetItem(Item.iItemId) == null)
                lstItems.Add(Item);
        }

        // the start (CSettings, Form1): the signed-in user, the station's files and folders, its mode, the translated buttons, the open screens and the program's events
        public string sUsrName = "";
        public string sPwd = "";
        public bool bFirstRun;
        public bool bNewVer;
        public bool bDevFlag;
        public bool bBeta;
        public bool bTempOffLine;
        public bool bSuspendRepl;
        public bool bStationIsSuspended;
        public string sXmlXslDir = "";
        public string sCssDir = "";
        public string sDataDir_LocalNetwork = "";
        public eStationMode_t eStationMode = eStationMode_t.Station;
        public int iCurrItem_Index;
        public string sTranslation_OK = "OK";
        public string sTranslation_Cancel = "Cancel";
        public string sTranslation_TryAgain = "Retry";
        public string sTranslation_Yes = "Yes";
        public string sTranslation_No = "No";
        public CProxyDetails ProxyDetails;
        public EZResMgr.CMsgs Msgs;
        public CForms Forms = new CForms();
        public CResChangedEvent ResChangedEvent = new CResChangedEvent();
        public CDisplayConnectToServer_Event DisplayConnectToServer_Event = new CDisplayConnectToServer_Event();
        public CMyPages MyPages = new CMyPages();

        /// <summary>The sign-in and licence kept between starts (CSettings.SerializeToFile / LoadFromFile).</summary>
        public string sSettingsDatPath
        {
            get { return sDataDir + "Settings.dat"; }
        }

        /// <summary>The XSL sheets of a language: a folder of its own under sXmlXslDir.</summary>
        public string sXmlXsl_Dir(eLang_t eLang)
        {
            return sXmlXslDir + eLang.ToString() + "\\";
        }

        // the slip printers (the cash register)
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

        public int iLang
        {
            get { return (int)eLang; }
        }

        // currencies: the country's, the rates of the others (by iCurrencyId), and Currencies (iCurrencyId, sShortDesc, sCurrencySymbol)
        public short iCountryCurrency = 1;
        public Array aExchangeRates = new decimal[] { 1, 1, 1, 1 };
        public DataSet dsCurrency;
        public CCurrencyInfoList lstCurrencyInfo = new CCurrencyInfoList();

        public string GetCurrencyShortDesc(short iCurrencyId)
        {
            return CurrencyField(iCurrencyId, "sShortDesc");
        }

        public string sCurrencySymbol
        {
            get { return GetCurrencySymbol(iCountryCurrency); }
        }

        public string GetCurrencySymbol(short iCurrencyId)
        {
            return CurrencyField(iCurrencyId, "sCurrencySymbol");
        }

        private string CurrencyField(short iCurrencyId, string sCol)
        {
            if (dsCurrency == null || dsCurrency.Tables.Count == 0)
                return "";
            DataRow[] adr = dsCurrency.Tables[0].Select("iCurrencyId = " + iCurrencyId.ToString());
            return adr.Length > 0 ? adr[0][sCol].ToString() : "";
        }
    }
}
