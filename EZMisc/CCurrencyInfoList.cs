using System.Collections.Generic;

namespace EZMisc
{
    /// <summary>The symbol and short name of each currency (by its number), as the main window sets them from the Currencies table.</summary>
    public class CCurrencyInfoList
    {
        public class CCurrencyInfo
        {
            public string sCurrencySymbol = "";
            public string sShortDesc = "";
        }

        private Dictionary<short, CCurrencyInfo> _lst = new Dictionary<short, CCurrencyInfo>();

        /// <summary>The currency iCurrencyId; an empty one where it was never set.</summary>
        public CCurrencyInfo GetCurrencyInfo(short iCurrencyId)
        {
            CCurrencyInfo o;
            return _lst.TryGetValue(iCurrencyId, out o) ? o : new CCurrencyInfo();
        }

        public void SetCurrencySymbol(short iCurrencyId, string sSymbol)
        {
            Get(iCurrencyId).sCurrencySymbol = sSymbol;
        }

        public void SetShortDesc(short iCurrencyId, string sShortDesc)
        {
            Get(iCurrencyId).sShortDesc = sShortDesc;
        }

        private CCurrencyInfo Get(short iCurrencyId)
        {
            if (!_lst.ContainsKey(iCurrencyId))
                _lst[iCurrencyId] = new CCurrencyInfo();
            return _lst[iCurrencyId];
        }
    }
}
