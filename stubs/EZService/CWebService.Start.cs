// Stand-in for the maker's online service (see CWebService.cs): the calls of the main window's start.
using System;
using System.Data;

namespace EZdb
{
    /// <summary>The stand-in's calls of the main window's start (Form1): the registration of a new property, the feature checks
    /// and the published version, which the maker's service decides, are refused or answer "nothing new".</summary>
    public partial class CWebService
    {
        /// <summary>The service is in this process: reached at the first try.</summary>
        public bool LoopConnect()
        {
            return IsOnLine;
        }

        /// <summary>The registration of a new property with the maker (a sign-up): always refused (0, no property).</summary>
        public int ItemRegistration(string sName, string sCityName, string sTel1, string sTel2, string sFax, string sSubItemsNames, string sSubItemsQty)
        {
            return 0;
        }

        /// <summary>A feature that the maker grants a property (e.g. IsUseCashReg): none is granted (0).</summary>
        public int GeneralCheck(short iItemId, string sCheck, string sValue1, string sValue2)
        {
            return 0;
        }

        /// <summary>The version the maker publishes: none newer than the station's own.</summary>
        public int GetPublishedVer(short iLang, int iClientVer, ref bool bCheckSoftwareUpdate)
        {
            bCheckSoftwareUpdate = false;
            return iClientVer;
        }

        /// <summary>The clients the service holds for the chain's property iItemId (those the stations replicated to it).</summary>
        public int iClientsCount(short iItemId)
        {
            lock (_oLock)
            {
                return Rows("Clients", "iItemId", iItemId).Count;
            }
        }
    }
}
